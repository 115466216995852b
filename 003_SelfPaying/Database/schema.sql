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
  clinic_type VARCHAR2(20),
  clinic_position VARCHAR2(40)
);

CREATE TABLE dept_dict (
  dept_code VARCHAR2(20),
  dept_name VARCHAR2(40),
  dept_rank NUMBER,
  outp_or_inp VARCHAR2(2)
);

CREATE TABLE staff_dict (
  user_name VARCHAR2(20),
  name VARCHAR2(20),
  title VARCHAR2(20),
  dept_code VARCHAR2(20),
  emp_no VARCHAR2(20),
  input_code VARCHAR2(20),
  job VARCHAR2(20),
  create_date DATE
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
  stop_date DATE,
  item_class VARCHAR2(2),
  item_name VARCHAR2(100),
  item_spec VARCHAR2(50),
  units VARCHAR2(10),
  input_code VARCHAR2(20)
);

-- 出诊医生排班: each schedule row with its clinic label's department and doctor
CREATE VIEW v_staff_dict_dr AS
SELECT r.*, i.clinic_type, i.doctor, i.clinic_dept, d.dept_code, d.dept_name, d.dept_rank,
       s.user_name, s.name, s.title
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label
  LEFT JOIN dept_dict d ON d.dept_code = i.clinic_dept
  LEFT JOIN staff_dict s ON s.user_name = i.doctor;

-- 当日出诊安排: each schedule row with its clinic label's doctor (no column shared with staff_dict)
CREATE VIEW v_arrange AS
SELECT r.clinic_date, r.clinic_label, r.time_desc, r.registration_limits, r.appointment_limits,
       r.current_no, r.registration_num, r.appointment_num, i.doctor
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label;

-- 病人主索引
CREATE TABLE pat_master_index (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  sex VARCHAR2(10),
  date_of_birth DATE,
  id_no VARCHAR2(20),
  charge_type VARCHAR2(20),
  create_date DATE,
  identity VARCHAR2(20),
  next_of_kin_phone VARCHAR2(20),
  operator VARCHAR2(20),
  inp_no VARCHAR2(20)
);

-- 挂号记录
CREATE TABLE clinic_master (
  visit_date DATE,
  visit_no NUMBER,
  clinic_label VARCHAR2(40),
  visit_time_desc VARCHAR2(20),
  serial_no NUMBER,
  serial_no_actual NUMBER,
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  sex VARCHAR2(10),
  age NUMBER,
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  insurance_no VARCHAR2(40),
  clinic_type VARCHAR2(20),
  first_visit_indicator NUMBER,
  visit_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  registration_status NUMBER,
  registering_date DATE,
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  clinic_charge NUMBER,
  clinic_no VARCHAR2(20),
  operator VARCHAR2(20),
  mode_code VARCHAR2(10),
  card_name VARCHAR2(40),
  mr_provided_indicator NUMBER,
  patient_source VARCHAR2(20),
  media_source VARCHAR2(20),
  clinic_self NUMBER,
  pay_way VARCHAR2(20),
  trade_no VARCHAR2(40),
  fund_fee NUMBER,
  cash_fee NUMBER,
  self_fee NUMBER,
  insur_flag NUMBER,
  returned_date DATE
);

-- 挂号的分时说明
CREATE TABLE tb_registrationresolve (
  visit_date DATE,
  visit_no NUMBER,
  visit_text VARCHAR2(40)
);

-- 退号记录
CREATE TABLE clinic_returned_acct (
  visit_date DATE,
  visit_no NUMBER,
  clinic_label VARCHAR2(40),
  time_desc VARCHAR2(20),
  patient_id VARCHAR2(20),
  patient_name VARCHAR2(40),
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  operator VARCHAR2(20),
  returned_date DATE,
  returned_operator VARCHAR2(20),
  pay_way VARCHAR2(20)
);

-- 挂号序号 (outpadm.visit_no)
CREATE SEQUENCE visit_no;

-- 门诊预交金收据
CREATE TABLE prepayment_rcpt (
  rcpt_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  transact_type VARCHAR2(20),
  transact_date DATE,
  pay_way VARCHAR2(20),
  amount NUMBER,
  operator_no VARCHAR2(20),
  card_no VARCHAR2(40),
  used_flag VARCHAR2(2),
  visit_id NUMBER,
  bank VARCHAR2(40),
  check_no VARCHAR2(20),
  refunded_rcpt_no VARCHAR2(20),
  acct_no VARCHAR2(40),
  addr VARCHAR2(100),
  check_div VARCHAR2(20),
  bank_code VARCHAR2(20),
  settled_no VARCHAR2(20),
  used_rcpt_no VARCHAR2(20),
  bank_auount_no VARCHAR2(40),
  invoice_no VARCHAR2(20),
  serial_no VARCHAR2(40),
  settled_pre_no VARCHAR2(20),
  settle_balance NUMBER,
  wx_order_no VARCHAR2(64)
);

-- 病人 (就诊卡)
CREATE TABLE pat_card_memo (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  sex VARCHAR2(8),
  date_of_birth DATE,
  id_no VARCHAR2(20),
  phone_number VARCHAR2(20),
  charge_type VARCHAR2(20),
  card_no VARCHAR2(40),
  card_type VARCHAR2(20),
  expiration_date DATE,
  nation VARCHAR2(20),
  identity VARCHAR2(20),
  flag VARCHAR2(10),
  operator VARCHAR2(20)
);

-- 门诊处方 (charge_indicator 0: 未收费)
CREATE TABLE outp_presc (
  visit_date DATE,
  visit_no NUMBER,
  charge_indicator NUMBER,
  charges NUMBER,
  serial_no VARCHAR2(20),
  presc_no NUMBER,
  item_no NUMBER,
  drug_code VARCHAR2(20),
  drug_name VARCHAR2(80),
  drug_spec VARCHAR2(40),
  units VARCHAR2(20),
  amount NUMBER
);

-- 门诊治疗
CREATE TABLE outp_treat_rec (
  visit_date DATE,
  visit_no NUMBER,
  charge_indicator NUMBER,
  charges NUMBER,
  serial_no VARCHAR2(20),
  item_no NUMBER,
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(20),
  amount NUMBER
);

-- 门诊处方明细
CREATE TABLE outp_presc_t (
  visit_date DATE,
  visit_no NUMBER,
  serial_no NUMBER,
  order_no NUMBER,
  presc_no NUMBER,
  drug_code VARCHAR2(20),
  ordered_by_dept VARCHAR2(20),
  ordered_by_doctor VARCHAR2(20),
  charge_indicator NUMBER
);

-- 门诊医嘱费用
CREATE TABLE outp_orders_costs (
  visit_date DATE,
  visit_no NUMBER,
  serial_no NUMBER,
  order_no NUMBER,
  item_class VARCHAR2(4),
  item_code VARCHAR2(20),
  charges NUMBER
);

-- 病人就诊卡
CREATE TABLE medical_card_memo (
  patient_id VARCHAR2(20),
  card_no VARCHAR2(40),
  card_type VARCHAR2(20),
  expiration_date DATE,
  account_status VARCHAR2(2),
  alergy_drugs VARCHAR2(100),
  diag1 VARCHAR2(100),
  diag2 VARCHAR2(100),
  diag3 VARCHAR2(100),
  blood_type VARCHAR2(10),
  account_pwd VARCHAR2(40),
  rcpt_no VARCHAR2(20),
  flag VARCHAR2(10),
  operator_no VARCHAR2(20),
  operate_date DATE,
  card_money NUMBER,
  psw VARCHAR2(40)
);

-- 预交金支付明细（POS、微信）
CREATE TABLE prepayment_rcpt_extend1 (
  pre1_id VARCHAR2(20),
  pre1_rcpt_no VARCHAR2(40),
  pre1_type VARCHAR2(10),
  pre1_wx_no VARCHAR2(64),
  pre1_wx_indent_no VARCHAR2(64),
  pre1_wx_serial_no VARCHAR2(64),
  pre1_pos_no VARCHAR2(40),
  pre1_batch_no VARCHAR2(40),
  pre1_reference_no VARCHAR2(40),
  pre1_pos_terminal_no VARCHAR2(40),
  pre1_business_no VARCHAR2(40),
  pre1_date VARCHAR2(20),
  pre1_time VARCHAR2(20)
);

-- 病人ID、预交金收据号
CREATE SEQUENCE sq_patid;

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
  charges NUMBER,
  item_code VARCHAR2(20),
  item_name VARCHAR2(100),
  item_spec VARCHAR2(50),
  units VARCHAR2(20),
  amount NUMBER,
  item_price NUMBER,
  price_quotiety NUMBER,
  billing_date_time DATE
);

-- 自助机收据号
CREATE SEQUENCE seq_rcpt_zzj;

-- 住院清单打印记录
CREATE TABLE inp_bill_detail_print (
  ibdp_id VARCHAR2(20),
  patient_id VARCHAR2(20),
  billing_date_time DATE,
  ibdp_print VARCHAR2(20)
);
