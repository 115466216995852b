-- Tables, views and sequences of the hospital database that the service's SQL reads and writes
-- (Oracle DDL, loaded by stubs/mariadb.sh into MariaDB in Oracle mode).

-- 号表: one row a clinic label, date and time of day
CREATE TABLE clinic_for_regist (
  clinic_date DATE,
  clinic_label VARCHAR2(40),
  time_desc VARCHAR2(20),
  registration_limits NUMBER,
  appointment_limits NUMBER,
  current_no NUMBER,
  registration_num NUMBER,
  appointment_num NUMBER
);

-- 号别
CREATE TABLE clinic_index (
  clinic_label VARCHAR2(40),
  clinic_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  clinic_type VARCHAR2(20)
);

CREATE TABLE dept_dict (
  dept_code VARCHAR2(20),
  dept_name VARCHAR2(40),
  dept_rank NUMBER
);

CREATE TABLE staff_dict (
  user_name VARCHAR2(20),
  name VARCHAR2(20),
  title VARCHAR2(20)
);

-- 号类的收费项目
CREATE TABLE clinic_type_setting (
  clinic_type VARCHAR2(20),
  charge_item VARCHAR2(20),
  price_item VARCHAR2(20)
);

CREATE TABLE price_list (
  item_code VARCHAR2(20),
  price NUMBER,
  stop_date DATE
);

-- 出诊医生排班: each schedule row with its clinic label's department and doctor
CREATE VIEW v_staff_dict_dr AS
SELECT r.*, i.clinic_type, i.doctor, i.clinic_dept, d.dept_code, d.dept_name, d.dept_rank,
       s.user_name, s.name, s.title
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label
  LEFT JOIN dept_dict d ON d.dept_code = i.clinic_dept
  LEFT JOIN staff_dict s ON s.user_name = i.doctor;

-- 门诊就诊记录
CREATE TABLE clinic_master (
  visit_date DATE,
  visit_no NUMBER,
  patient_id VARCHAR2(20),
  clinic_no VARCHAR2(20)
);

-- 门诊处方 (药品)
CREATE TABLE outp_presc (
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  presc_no NUMBER,
  item_no NUMBER,
  drug_code VARCHAR2(20),
  drug_name VARCHAR2(80),
  drug_spec VARCHAR2(40),
  units VARCHAR2(20),
  amount NUMBER,
  charges NUMBER,
  charge_indicator NUMBER
);

-- 门诊治疗项目
CREATE TABLE outp_treat_rec (
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  item_no NUMBER,
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(20),
  amount NUMBER,
  charges NUMBER,
  charge_indicator NUMBER
);

-- 门诊收据主记录
CREATE TABLE outp_rcpt_master (
  rcpt_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  unit_in_contract VARCHAR2(20),
  visit_date DATE,
  total_costs NUMBER,
  total_charges NUMBER,
  operator_no VARCHAR2(20)
);

-- 门诊收据的支付方式
CREATE TABLE outp_payments_money (
  rcpt_no VARCHAR2(20),
  payment_no NUMBER,
  money_type VARCHAR2(20),
  payment_amount NUMBER,
  refunded_amount NUMBER,
  prepay_no VARCHAR2(20),
  yj_flag VARCHAR2(10),
  yj_dt_impback DATE
);

-- 门诊收据明细
CREATE TABLE outp_bill_items (
  visit_date DATE,
  visit_no NUMBER,
  rcpt_no VARCHAR2(20),
  item_no NUMBER,
  item_class VARCHAR2(10),
  class_on_rcpt VARCHAR2(10),
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  amount NUMBER,
  units VARCHAR2(20),
  performed_by VARCHAR2(20),
  costs NUMBER,
  charges NUMBER,
  confirmed_operator VARCHAR2(20),
  confirmed_datetime DATE,
  invoice_no VARCHAR2(20),
  flag VARCHAR2(10),
  repetition NUMBER,
  class_on_reckoning VARCHAR2(10),
  subj_code VARCHAR2(10),
  price_quotiety NUMBER,
  item_price NUMBER,
  order_no NUMBER,
  sub_order_no NUMBER,
  printed_rcpt_no VARCHAR2(20),
  administration VARCHAR2(40)
);

-- 病人主索引
CREATE TABLE pat_master_index (
  patient_id VARCHAR2(20),
  inp_no VARCHAR2(20),
  name VARCHAR2(40),
  sex VARCHAR2(10),
  date_of_birth DATE,
  id_no VARCHAR2(20),
  charge_type VARCHAR2(20)
);

-- 住院就诊记录
CREATE TABLE pat_visit (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  dept_admission_to VARCHAR2(20),
  admission_date_time DATE,
  discharge_date_time DATE,
  bedno VARCHAR2(20),
  total_payments NUMBER
);

-- 住院费用明细
CREATE TABLE inp_bill_detail (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  rcpt_no VARCHAR2(20),
  charges NUMBER
);

-- 预交金
CREATE TABLE prepayment_rcpt (
  patient_id VARCHAR2(20),
  rcpt_no VARCHAR2(20),
  card_no VARCHAR2(40),
  amount NUMBER,
  transact_type VARCHAR2(20),
  pay_way VARCHAR2(20),
  transact_date DATE,
  operator_no VARCHAR2(20),
  visit_id NUMBER,
  used_flag VARCHAR2(1)
);

-- 就诊卡的病人
CREATE TABLE pat_card_memo (
  card_no VARCHAR2(40),
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  date_of_birth DATE,
  identity VARCHAR2(20),
  charge_type VARCHAR2(20)
);

-- 就诊卡
CREATE TABLE medical_card_memo (
  card_no VARCHAR2(40),
  card_type VARCHAR2(20),
  account_status VARCHAR2(1)
);

-- 自助机收据号
CREATE SEQUENCE seq_rcpt_zzj;
