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
  stop_date DATE,
  item_spec VARCHAR2(40),
  units VARCHAR2(10),
  start_date DATE,
  class_on_outp_rcpt VARCHAR2(10),
  class_on_reckoning VARCHAR2(10),
  subj_code VARCHAR2(10)
);

-- 出诊医生排班: each schedule row with its clinic label's department and doctor
CREATE VIEW v_staff_dict_dr AS
SELECT r.*, i.clinic_type, i.doctor, i.clinic_dept, d.dept_code, d.dept_name, d.dept_rank,
       s.user_name, s.name, s.title
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label
  LEFT JOIN dept_dict d ON d.dept_code = i.clinic_dept
  LEFT JOIN staff_dict s ON s.user_name = i.doctor;

-- 患者主索引
CREATE TABLE pat_master_index (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  id_no VARCHAR2(20),
  identity VARCHAR2(20),
  charge_type VARCHAR2(20)
);

-- 门诊就诊记录
CREATE TABLE clinic_master (
  visit_date DATE,
  visit_no NUMBER,
  patient_id VARCHAR2(20),
  registering_date DATE
);

-- 门诊处方（未收费）
CREATE TABLE outp_presc_t (
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  presc_no NUMBER,
  item_no NUMBER,
  item_class VARCHAR2(2),
  drug_code VARCHAR2(20),
  drug_name VARCHAR2(80),
  drug_spec VARCHAR2(40),
  firm_id VARCHAR2(20),
  units VARCHAR2(10),
  repetition NUMBER,
  abidance NUMBER,
  dosage NUMBER,
  dosage_units VARCHAR2(10),
  administration VARCHAR2(20),
  frequency VARCHAR2(20),
  order_no NUMBER,
  dispensary VARCHAR2(20),
  charge_indicator NUMBER
);

-- 门诊治疗项目（未收费）
CREATE TABLE outp_treat_rec_t (
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  item_no NUMBER,
  item_class VARCHAR2(2),
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(10),
  frequency VARCHAR2(20),
  appoint_no VARCHAR2(20),
  charge_indicator NUMBER
);

-- 门诊医嘱费用
CREATE TABLE outp_orders_costs (
  patient_id VARCHAR2(20),
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  order_class VARCHAR2(2),
  order_no NUMBER,
  order_sub_no NUMBER,
  item_no NUMBER,
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(10),
  amount NUMBER,
  costs NUMBER,
  charges NUMBER,
  performed_by VARCHAR2(20),
  ordered_by_dept VARCHAR2(20),
  ordered_by_doctor VARCHAR2(20),
  class_on_rcpt VARCHAR2(10),
  charge_indicator NUMBER
);

-- 门诊病历
CREATE TABLE outp_mr (
  patient_id VARCHAR2(20),
  visit_date DATE,
  visit_no NUMBER,
  diag_desc VARCHAR2(200),
  illness_desc VARCHAR2(200),
  med_history VARCHAR2(200),
  anamnesis VARCHAR2(200),
  advice VARCHAR2(200),
  body_exam VARCHAR2(200),
  individual VARCHAR2(200)
);

CREATE TABLE diagnosis_dict (
  diagnosis_code VARCHAR2(20),
  diagnosis_name VARCHAR2(100)
);

CREATE TABLE administration_dict (
  administration_code VARCHAR2(20),
  administration_name VARCHAR2(40)
);

CREATE TABLE perform_freq_dict (
  serial_no NUMBER,
  freq_desc VARCHAR2(20)
);

-- 收费项目大类
CREATE TABLE bill_item_class_dict (
  class_code VARCHAR2(2),
  class_name VARCHAR2(20)
);

CREATE SEQUENCE sq_rcpt_number;

CREATE SEQUENCE visit_no;

-- 门诊收据
CREATE TABLE outp_rcpt_master (
  rcpt_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  visit_date DATE,
  total_costs NUMBER,
  total_charges NUMBER,
  name_phonetic VARCHAR2(40),
  insur_flag NUMBER,
  charge_indicator NUMBER,
  operator_no VARCHAR2(20)
);

-- 待发药处方
CREATE TABLE drug_presc_master_temp (
  presc_date DATE,
  presc_no NUMBER,
  dispensary VARCHAR2(20),
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  presc_type NUMBER,
  presc_attr VARCHAR2(20),
  presc_source NUMBER,
  repetition NUMBER,
  costs NUMBER,
  payments NUMBER,
  ordered_by VARCHAR2(20),
  prescribed_by VARCHAR2(20),
  entered_by VARCHAR2(20),
  doctor_user VARCHAR2(20),
  rcpt_no VARCHAR2(20),
  count_per_repetition NUMBER,
  clinic_no VARCHAR2(20),
  is_send NUMBER,
  send_win_no VARCHAR2(10)
);

CREATE TABLE drug_presc_detail_temp (
  presc_date DATE,
  presc_no NUMBER,
  item_no NUMBER,
  drug_code VARCHAR2(20),
  drug_spec VARCHAR2(40),
  drug_name VARCHAR2(80),
  firm_id VARCHAR2(20),
  package_spec VARCHAR2(40),
  package_units VARCHAR2(10),
  quantity NUMBER,
  costs NUMBER,
  payments NUMBER,
  administration VARCHAR2(100),
  order_no NUMBER,
  order_sub_no NUMBER,
  dosage_each NUMBER,
  dosage_units VARCHAR2(10),
  frequency VARCHAR2(20),
  freq_detail VARCHAR2(20),
  batch_no VARCHAR2(20),
  flag VARCHAR2(2),
  presc_psno NUMBER,
  skintest NUMBER,
  purchase_price_amt NUMBER,
  diag_desc VARCHAR2(200),
  skin_flag VARCHAR2(2),
  round_amt NUMBER,
  yj_flag VARCHAR2(2),
  yj_dt_impback DATE
);

-- 门诊医嘱主记录
CREATE TABLE outp_order_desc (
  visit_date DATE,
  visit_no NUMBER,
  patient_id VARCHAR2(20),
  presc_indicator NUMBER,
  presc_attr VARCHAR2(20),
  ordered_by_dept VARCHAR2(20),
  ordered_by_doctor VARCHAR2(20),
  rcpt_no VARCHAR2(20),
  clinic_no VARCHAR2(20)
);

-- 门诊收费明细
CREATE TABLE outp_bill_items (
  visit_date DATE,
  visit_no NUMBER,
  rcpt_no VARCHAR2(20),
  item_no NUMBER,
  item_class VARCHAR2(2),
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  amount NUMBER,
  units VARCHAR2(10),
  performed_by VARCHAR2(20),
  costs NUMBER,
  charges NUMBER,
  flag NUMBER,
  repetition NUMBER,
  class_on_rcpt VARCHAR2(10),
  class_on_reckoning VARCHAR2(10),
  subj_code VARCHAR2(10),
  price_quotiety NUMBER,
  item_price NUMBER,
  order_no NUMBER,
  administration VARCHAR2(100),
  data_source NUMBER,
  ordered_by_doctor VARCHAR2(20),
  ordered_by_dept VARCHAR2(20),
  writeoff NUMBER,
  clinic_item_name VARCHAR2(80),
  clinic_item_code VARCHAR2(20),
  fee NUMBER,
  feein NUMBER,
  feeout NUMBER,
  selfpay2 NUMBER,
  state NUMBER,
  fee_type VARCHAR2(10)
);

-- 门诊收据的支付方式
CREATE TABLE outp_payments_money (
  rcpt_no VARCHAR2(20),
  payment_no NUMBER,
  money_type VARCHAR2(20),
  payment_amount NUMBER,
  refunded_amount NUMBER
);

-- 检查申请与项目
CREATE TABLE exam_appoints (
  exam_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  costs NUMBER,
  charges NUMBER,
  billing_indicator NUMBER
);

CREATE TABLE exam_items (
  exam_no VARCHAR2(20),
  billing_indicator NUMBER
);

-- 检验申请与项目
CREATE TABLE lab_test_master (
  test_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  billing_indicator NUMBER
);

CREATE TABLE lab_test_items (
  test_no VARCHAR2(20),
  billing_indicator NUMBER
);

-- 住院就诊记录
CREATE TABLE pat_visit (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  admission_date_time DATE,
  discharge_date_time DATE,
  dept_admission_to VARCHAR2(20),
  charge_type VARCHAR2(20)
);

-- 住院诊断
CREATE TABLE diagnosis (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  diagnosis_type VARCHAR2(2),
  diagnosis_desc VARCHAR2(200)
);

-- 在院病人
CREATE TABLE pats_in_hospital (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  prepayments NUMBER,
  total_charges NUMBER
);

-- 住院预交金收据
CREATE TABLE prepayment_rcpt (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  transact_type VARCHAR2(10),
  transact_date DATE,
  amount NUMBER
);

-- 住院费用明细
CREATE TABLE inp_bill_detail (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  billing_date_time DATE,
  rcpt_no VARCHAR2(20),
  class_on_inp_rcpt VARCHAR2(10),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(10),
  item_price NUMBER,
  amount NUMBER,
  charges NUMBER
);

-- 住院收据费用分类
CREATE TABLE inp_rcpt_fee_dict (
  fee_class_code VARCHAR2(10),
  fee_class_name VARCHAR2(40)
);
